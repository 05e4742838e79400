<spritesheet name="logo">
	<sprite name="logo">
		<texture name=".\textures\logo.png">
			<transparent>255,0,255</transparent>
		</texture>
		<animation name="base"><frame><x>0</x><y>0</y><w>833</w><h>644</h></frame></animation>
	</sprite>
</spritesheet>
