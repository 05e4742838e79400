<spritesheet name="pitch3">
	<sprite name="pitch3">
		<texture name=".\textures\pitch3.png">
			<transparent>255,0,255</transparent>
		</texture>
		<animation name="base"><frame><x>0</x><y>0</y><w>80</w><h>200</h></frame></animation>
	</sprite>
</spritesheet>
