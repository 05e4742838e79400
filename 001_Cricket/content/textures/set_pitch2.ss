<spritesheet name="pitch2">
	<sprite name="pitch2">
		<texture name=".\textures\pitch2.png">
			<transparent>255,0,255</transparent>
		</texture>
		<animation name="base"><frame><x>0</x><y>0</y><w>80</w><h>200</h></frame></animation>
	</sprite>
</spritesheet>
